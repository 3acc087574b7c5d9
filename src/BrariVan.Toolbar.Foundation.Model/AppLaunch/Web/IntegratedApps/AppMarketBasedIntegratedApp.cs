/*
 * Presents another web app as an embedded app that opens at one given URL. The constructor builds
 * new web and window launch details from the wrapped app's details, changing only the startup
 * script and the popup flag, and later reads return those objects. Name, key, id and display name
 * use the constructor overrides when they are not null and otherwise fall back to the wrapped app.
 * All location members are fixed to the one URL, and most of the remaining members read the
 * wrapped app again on each access.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps {
    /// <summary>
    /// Wraps a marketplace app as an embedded app with its own single URL, and optional title, name
    /// and key; every other member is taken from the wrapped app.
    /// </summary>
    internal sealed class AppMarketBasedIntegratedApp : IWebApp {
        /// <summary>
        /// Read on every access by the pass-through members, so changes to the wrapped app show
        /// through everywhere except the two launch-detail objects built in the constructor.
        /// </summary>
        private readonly IWebApp _appMarketApp;
        /// <summary>
        /// These three are null when there is no override, and the getters fall back with `??`. An
        /// empty string is not null, so it does override: a title of "" makes DisplayName return
        /// "".
        /// </summary>
        private readonly string _title;
        private readonly string _name;
        private readonly string _appKey;
        /// <summary>
        /// Injected in place of the wrapped app's startup script; scrolls the page to the top after
        /// 200 ms.
        /// </summary>
        private const string AppMarketWindowScrollFixerScript = "window.setTimeout('window.scrollTo(0,0);', 200);";

        /// <summary>
        /// appMarketApp and its MagnetoAppLaunchDetails are dereferenced during construction, so a
        /// null for either throws here rather than on a later access.
        /// </summary>
        public AppMarketBasedIntegratedApp([NotNull] IWebApp appMarketApp, [NotNull] string url, bool isPopup = true, string title = null, string name = null, string appKey = null) {
            // This must be assigned before the two launch-detail objects below are built, because
            // both are read from it.
            _appMarketApp = appMarketApp;
            // The given URL becomes the only location, so location lookups and custom locations
            // never reach the wrapped app.
            DefaultLocation = new AppLocation("Default", url, 0);
            Locations = new [] { DefaultLocation };
            // Locations and PredefinedLocations hold the same array instance, so changing an
            // element through one is visible through the other.
            PredefinedLocations = Locations;
            // An empty array rather than null, so enumerating CustomLocations yields nothing.
            CustomLocations = new AppLocation[0];
            _title = title;
            _name = name;
            _appKey = appKey;
            // Built once from the wrapped app's web details as they are now, and WebAppDetails
            // returns this same object on every read.
            WebAppDetails = CreateWebAppDetailsFromSource(_appMarketApp.WebAppDetails);
            // Copies the wrapped app's window settings and changes only the popup flag, which
            // defaults to true.
            MagnetoAppLaunchDetails = new MagnetoAppLaunchDetails(_appMarketApp.MagnetoAppLaunchDetails.CalculatedEntryPointKey, _appMarketApp.MagnetoAppLaunchDetails.BundleAppKey, _appMarketApp.MagnetoAppLaunchDetails.InitialWidth, _appMarketApp.MagnetoAppLaunchDetails.InitialHeight, _appMarketApp.MagnetoAppLaunchDetails.IsInitiallyMaximized, isPopup, _appMarketApp.MagnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch, _appMarketApp.MagnetoAppLaunchDetails.ApplyDefaultLayoutOnLaunch, _appMarketApp.MagnetoAppLaunchDetails.WorkspaceDetails);
        }

        /// <summary>
        /// For example, a null name with a wrapped Name of "Reports" gives "Reports", while a name
        /// of "Sales" gives "Sales".
        /// </summary>
        public string Name {
            get { return _name ?? _appMarketApp.Name; }
        }

        /// <summary>
        /// This has no override, so when a name override is given, Name and LongName can differ.
        /// </summary>
        public string LongName {
            get { return _appMarketApp.LongName; }
        }

        /// <summary>
        /// With an override key, AppKey and AppId are both derived from it, while
        /// GetServerRepresentation and the other members still describe the wrapped app.
        /// </summary>
        public string AppKey {
            get { return _appKey ?? _appMarketApp.AppKey; }
        }

        public int AppId {
            // With an override key, the id is that key's string hash, so it can clash with other
            // ids and is not stable across runtimes that randomise string hashing.
            get { return _appKey?.GetHashCode() ?? _appMarketApp.AppId; }
        }

        /// <summary>
        /// Only DisplayName uses the title override; Description, LongName and Keywords stay as the
        /// wrapped app reports them.
        /// </summary>
        public string DisplayName {
            get { return _title ?? _appMarketApp.DisplayName; }
        }

        public string Keywords {
            get { return _appMarketApp.Keywords; }
        }

        /// <summary>
        /// These four get-only properties are set once in the constructor and all point at the
        /// single location built from the given URL.
        /// </summary>
        public AppLocation DefaultLocation { get; }
        public AppLocation[] Locations { get; }
        public AppLocation[] PredefinedLocations { get; }
        public AppLocation[] CustomLocations { get; }

        /// <summary>
        /// Always reported as embedded, whatever the wrapped app says.
        /// </summary>
        public bool IsEmbeddedApp {
            get { return true; }
        }

        public void Accept(ILaunchableVisitor visitor) {
            // Cast chooses the IWebApp overload so visitors treat this wrapper as an ordinary web
            // app.
            visitor.Visit(this);
        }

        public AppLocation GetLocation(string locationName) {
            // The name is ignored; every lookup returns the single default location.
            return DefaultLocation;
        }

        public IWebAppLaunchDetails WebAppDetails { get; }
        /// <summary>
        /// This keeps the popup flag passed to the constructor for the life of the wrapper, even if
        /// the wrapped app's own window details later change.
        /// </summary>
        public IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }

        public bool CidpSupported {
            get { return _appMarketApp.CidpSupported; }
        }

        public bool UsesBrandbar {
            get { return _appMarketApp.UsesBrandbar; }
        }

        /// <summary>
        /// Builds new launch details from the source with every value kept except the startup
        /// script, which becomes the scroll fix.
        /// </summary>
        private IWebAppLaunchDetails CreateWebAppDetailsFromSource(IWebAppLaunchDetails webAppDetails) {
            // The arguments are positional, so the scroll script must stay in the startup-script
            // slot. Moving any argument could silently swap values of the same type without a
            // compile error.
            var details = new WebAppLaunchDetails(webAppDetails.IsResizable, webAppDetails.ScrollBarMode, webAppDetails.UseAdkWrapper, webAppDetails.Width, webAppDetails.Height, webAppDetails.InitialWindowState, webAppDetails.BrowserTechnology,
                webAppDetails.TrackTimeout, webAppDetails.SessionTimeout, webAppDetails.StartupAuthenticationType, webAppDetails.ExpiredSsoCookieStrategy, webAppDetails.PreloadEnabled, webAppDetails.LaunchExclusively,
                AppMarketWindowScrollFixerScript, webAppDetails.OmitAppmarketUrlParameter);
            return details;
        }

        public bool CanRunWithoutWebSso {
            get { return _appMarketApp.CanRunWithoutWebSso; }
        }

        public ProgressType ProgressType {
            get { return _appMarketApp.ProgressType; }
        }

        public string Version {
            get {
                return _appMarketApp.Version;
            }
        }

        public LaunchRestrictionReason? LaunchRestrictionReason
        {
            get { return _appMarketApp.LaunchRestrictionReason; }
        }

        public AppType Type
        {
            get { return _appMarketApp.Type; }
        }

        public string Description
        {
            get { return _appMarketApp.Description; }
        }

        public byte[] ImageData
        {
            get { return _appMarketApp.ImageData; }
        }

        /// <summary>
        /// This is passed through unchanged even though IsEmbeddedApp is fixed to true.
        /// </summary>
        public bool IsWebApp
        {
            get { return _appMarketApp.IsWebApp; }
        }

        public System.DateTimeOffset? LastLoginTime
        {
            get { return _appMarketApp.LastLoginTime; }
        }

        public bool ShowLastLoginTime
        {
            get { return _appMarketApp.ShowLastLoginTime; }
        }

        public bool SkipSplashScreen
        {
            get { return _appMarketApp.SkipSplashScreen; }
        }

        public StartupTokenDetails StartupTokenDetails
        {
            get { return _appMarketApp.StartupTokenDetails; }
        }

        public RequiredAuthentication RequiredAuthentication
        {
            get { return _appMarketApp.RequiredAuthentication; }
        }

        public System.TimeSpan? InactivityTimeout
        {
            get { return _appMarketApp.InactivityTimeout; }
        }

        public bool IsSingleWindow
        {
            get { return _appMarketApp.IsSingleWindow; }
        }

        public bool SkipAppTracking
        {
            get { return _appMarketApp.SkipAppTracking; }
        }

        public string MoreInfoUrl
        {
            get { return _appMarketApp.MoreInfoUrl; }
        }

        /// <summary>
        /// This comes from the wrapped app while CustomLocations is always empty, so it can report
        /// true with no custom location available.
        /// </summary>
        public bool SupportCustomLocations
        {
            get { return _appMarketApp.SupportCustomLocations; }
        }

        public bool SupportsLaunchOnStartup
        {
            get { return _appMarketApp.SupportsLaunchOnStartup; }
        }

        public bool SupportsSecondaryLogin
        {
            get { return _appMarketApp.SupportsSecondaryLogin; }
        }

        public bool AllowLaunch
        {
            get { return _appMarketApp.AllowLaunch; }
        }

        public bool AllowView
        {
            get { return _appMarketApp.AllowView; }
        }

        public bool IsBrowsable
        {
            get { return _appMarketApp.IsBrowsable; }
        }

        public bool IsDesktopService
        {
            get { return _appMarketApp.IsDesktopService; }
        }

        public bool IsAttachedApp
        {
            get { return _appMarketApp.IsAttachedApp; }
        }

        public bool IsLogsRetrievalEnabled
        {
            get { return _appMarketApp.IsLogsRetrievalEnabled; }
        }

        public string[] PluginAppKeys
        {
            get { return _appMarketApp.PluginAppKeys; }
        }

        public bool LaunchOnStartup
        {
            get { return _appMarketApp.LaunchOnStartup; }
        }

        public int Position
        {
            get { return _appMarketApp.Position; }
        }

        /// <summary>
        /// This is the wrapped app's name, whereas DefaultLocation is always named "Default".
        /// GetLocation ignores names, so the two never get compared here.
        /// </summary>
        public string DefaultLocationName
        {
            get { return _appMarketApp.DefaultLocationName; }
        }

        public bool IsShortcut
        {
            get { return _appMarketApp.IsShortcut; }
        }

        public bool IsFavorite
        {
            get { return _appMarketApp.IsFavorite; }
        }

        public bool IsVisibleInMyApps
        {
            get { return _appMarketApp.IsVisibleInMyApps; }
        }

        public bool IsFeatured
        {
            get { return _appMarketApp.IsFeatured; }
        }

        public string LogDirectory
        {
            get { return _appMarketApp.LogDirectory; }
        }

        public bool CanRepairApp
        {
            get { return _appMarketApp.CanRepairApp; }
        }

        /// <summary>
        /// Always false, since the wrapper holds only one location.
        /// </summary>
        public bool IsMultiConfigApp
        {
            get { return false; }
        }

        /// <summary>
        /// This is read live from the wrapped app, while WebAppDetails carries its own
        /// LaunchExclusively value captured at construction, so the two can disagree if the wrapped
        /// app changes.
        /// </summary>
        public bool LaunchExclusively
        {
            get { return _appMarketApp.LaunchExclusively; }
        }

        public System.DateTimeOffset? LastUpdated
        {
            get { return _appMarketApp.LastUpdated; }
        }

        public List<AppAttribute> Attributes
        {
            get { return _appMarketApp.Attributes; }
        }

        public AppRestrictions AppRestrictions
        {
            get { return _appMarketApp.AppRestrictions; }
        }

        public int Rank
        {
            get { return _appMarketApp.Rank; }
        }

        /// <summary>
        /// This returns the wrapped app's settings, so it reflects none of the overridden URL,
        /// title, name, key or popup flag.
        /// </summary>
        public IAppSettingsDto GetServerRepresentation()
        {
            return _appMarketApp.GetServerRepresentation();
        }

        /// <summary>
        /// This is the wrapped app's URL, not the URL given to this wrapper.
        /// </summary>
        public string GetDefaultUrlForCustomLocation()
        {
            return _appMarketApp.GetDefaultUrlForCustomLocation();
        }

        public string[] RealtedApplicationKeys
        {
            get { return _appMarketApp.RealtedApplicationKeys; }
        }

        public IEnumerable<ISystemRequirementDto> SystemRequirements
        {
            get { return _appMarketApp.SystemRequirements; }
        }

        public AppInteropDetails InteropDetails
        {
            get { return _appMarketApp.InteropDetails; }
        }

        /// <summary>
        /// Like the other pass-through members, this reads the wrapped app each time rather than a
        /// value stored here.
        /// </summary>
        public bool IsToolbarComponent
        {
            get { return _appMarketApp.IsToolbarComponent; }
        }
    }
}
