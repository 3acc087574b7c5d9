/*
 * Declares contracts, as interfaces and enums only, for toolbar apps and how they launch: packaged
 * apps, packaged Java apps, web apps and their browser engines, plus a flat app-details record and
 * the app cache. Each app type is an ILaunchable that takes an ILaunchableVisitor. Each launch
 * message is an ILaunchMessage that takes an ILaunchMessageVisitor, so code can handle each kind
 * through a visitor. A message carries launch details, either as a property or through a method.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp
{
    /// <summary>
    /// A packaged app is a toolbar app and a launchable at once, and its IVisitable base lets code
    /// that dispatches through ILaunchableVisitor treat it as its own case.
    /// </summary>
    public interface IPackagedApp : IToolbarApp, ILaunchable, BrariVan.Toolbar.Foundation.IVisitable<ILaunchableVisitor>
    {
        /// <summary>
        /// The interface does not tie this single default location to the PackageLocations array;
        /// whether it is one of the array's entries is left to the implementer.
        /// </summary>
        IPackageLocation DefaultPackageLocation { get; }
        IPackageLocation[] PackageLocations { get; }
        /// <summary>
        /// The same flag name appears here, on IPackagedAppLaunchMessage and on IAppDetails.
        /// </summary>
        bool IsChecksumVerificationNecessary { get; }
    }
    /// <summary>
    /// Holds the strings that describe a package and how to run it (version, URL, executable name,
    /// working directory, custom parameters), together with its verification info.
    /// </summary>
    public interface IPackagedAppLaunchDetails
    {
        PackageVerificationInfo PackageVerificationInfo { get; }
        string PackageVersion { get; }
        string PackageCustomParameters { get; }
        string ExecutableName { get; }
        string PackageUrl { get; }
        string WorkingDir { get; }
    }
    public interface IPackagedAppLaunchMessage : ILaunchMessage, BrariVan.Toolbar.Foundation.IVisitable<ILaunchMessageVisitor>
    {
        bool RunUnderToolbarJobObject { get; }
        bool IsChecksumVerificationNecessary { get; }
        /// <summary>
        /// The details come from a method here, whereas IWebAppLaunchMessage exposes its details as
        /// the WebAppDetails property.
        /// </summary>
        IPackagedAppLaunchDetails GetLaunchDetails();
    }
}
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava
{
    /// <summary>
    /// Because it extends IPackagedAppLaunchMessage, a Java message carries both the package
    /// details from GetLaunchDetails and the Java-specific JavaAppDetails. It already inherits
    /// ILaunchMessage and IVisitable through that base, so listing them again changes nothing.
    /// </summary>
    public interface IPackagedJavaAppLaunchMessage : BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp.IPackagedAppLaunchMessage, ILaunchMessage, BrariVan.Toolbar.Foundation.IVisitable<ILaunchMessageVisitor>
    {
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java.IJavaAppLaunchDetails JavaAppDetails { get; }
    }
}
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    /// <summary>
    /// Resolves a BrowserEngineDescriptor from an engine type and an optional version alias. The
    /// Chromium host versions it works with are handed in as package locations through
    /// SetChromiumHostVersions.
    /// </summary>
    public interface IBrowserEngineDescriptorsFactory
    {
        void SetChromiumHostVersions(PackageLocation[] chromiumHostVersions);
        /// <summary>
        /// versionAlias defaults to null. The string properties below expose the named aliases,
        /// with separate 64-bit variants.
        /// </summary>
        BrowserEngineDescriptor GetEngineDescriptor(BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web.BrowserEngineType type, string versionAlias = null);

        /// <summary>
        /// Ready-made descriptors: three for Chromium (default, previous, latest) and two for IE
        /// (default, compatible).
        /// </summary>
        BrowserEngineDescriptor DefaultChromium { get; }
        BrowserEngineDescriptor PreviousChromium { get; }
        BrowserEngineDescriptor LatestChromium { get; }
        BrowserEngineDescriptor DefaultIE { get; }
        BrowserEngineDescriptor CompatibleIE { get; }
        string DefaultVersionAlias { get; }
        string LatestVersionAlias { get; }
        string PreviousVersionAlias { get; }
        string LatestX64BitVersionAlias { get; }
        string PreviousX64BitVersionAlias { get; }
        string DefaultX64BitVersionAlias { get; }
    }
    /// <summary>
    /// Takes the available versions as package locations, and ClarifyVersion maps an alias string
    /// to a version string.
    /// </summary>
    public interface IElectronEngineVersionProvider
    {
        void SetAvailableVersions(IPackageLocation[] getPackageLocations);
        string ClarifyVersion(string originalAlias);
    }
    /// <summary>
    /// A web app exposes its launch settings as WebAppDetails. UsesBrandbar shares its name with
    /// the settable flag on IAppDetails.
    /// </summary>
    public interface IWebApp : BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.IMagnetoApp, IToolbarApp, ILaunchable, BrariVan.Toolbar.Foundation.IVisitable<ILaunchableVisitor>
    {
        IWebAppLaunchDetails WebAppDetails { get; }
        bool UsesBrandbar { get; }
    }
    /// <summary>
    /// Several members share a type with IAppDetails members but have different names, such as
    /// IsResizable/Resizeable, Width/WindowWidth and PreloadEnabled/WebAppPreloadEnabled. A search
    /// by one name misses the other side.
    /// </summary>
    public interface IWebAppLaunchDetails
    {
        bool IsResizable { get; }
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.ScrollBarMode ScrollBarMode { get; }
        bool UseAdkWrapper { get; }
        int Width { get; }
        int Height { get; }
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.BrowserTechnology BrowserTechnology { get; }
        bool TrackTimeout { get; }
        /// <summary>
        /// Nullable, so an absent timeout is null rather than a zero TimeSpan.
        /// </summary>
        System.Nullable<System.TimeSpan> SessionTimeout { get; }
        BrariVan.Toolbar.DataAccess.AppInitialWindowState InitialWindowState { get; }
        BrariVan.Toolbar.Applications.Contracts.MyApps.WebAuthenticationType StartupAuthenticationType { get; }
        BrariVan.Toolbar.Applications.Contracts.MyApps.ExpiredSsoCookieStrategy ExpiredSsoCookieStrategy { get; }
        bool PreloadEnabled { get; }
        bool LaunchExclusively { get; }
        string CustomStartupScript { get; }
        bool OmitAppmarketUrlParameter { get; }
        string[] SamlCookieDomains { get; }
        bool AnalyticInjection { get; }
    }
    /// <summary>
    /// A web launch message carries both the app and its details. IsMultiConfigApp has a matching
    /// flag on IAppDetails.
    /// </summary>
    public interface IWebAppLaunchMessage : ILaunchMessage, BrariVan.Toolbar.Foundation.IVisitable<ILaunchMessageVisitor>
    {
        IWebAppLaunchDetails WebAppDetails { get; }
        bool IsMultiConfigApp { get; }
        IWebApp WebApp { get; }
    }
    /// <summary>
    /// Default is 0, so an unset field of this type reads as Default.
    /// </summary>
    public enum ScrollBarMode
    {
        Default = 0,
        Hidden = 1,
        Forced = 2,
    }
}
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    /// <summary>
    /// DoNothing is 0, so an unset strategy means doing nothing.
    /// </summary>
    public enum ExpiredSsoCookieStrategy
    {
        DoNothing = 0,
        RestartApp = 1,
    }
    /// <summary>
    /// A flat record of one app's data. Only the last four members (LongName, AnalyticInjection,
    /// CidpSupported, UsesBrandbar) have setters, so they are the only ones writable through this
    /// interface.
    /// </summary>
    public interface IAppDetails
    {
        int AppId { get; }
        AppType AppType { get; }
        string Name { get; }
        string DisplayName { get; }
        string AppKey { get; }
        string Description { get; }
        string Keywords { get; }
        string MoreInfoUrl { get; }
        string Version { get; }
        AppLocation[] Locations { get; }
        PackageLocation[] PackageLocations { get; }
        string[] PluginAppKeys { get; }
        bool LaunchOnStartup { get; }
        int Position { get; }
        string DefaultLocationName { get; }
        bool IsFeatured { get; }
        bool HideFromMyApps { get; }
        bool IsBrowsable { get; }
        bool IsDetachedFromToolbar { get; }
        bool AllowLaunch { get; }
        bool AllowView { get; }
        /// <summary>
        /// Nullable, with no time meaning null; ShowLastLoginTime is a separate flag beside it.
        /// </summary>
        System.Nullable<System.DateTimeOffset> LastLoginTime { get; }
        bool ShowLastLoginTime { get; }
        bool SkipSplashScreen { get; }
        bool CanRunWithoutWebSso { get; }
        StartupTokenDetails StartupTokenDetails { get; }
        BrariVan.Toolbar.DataAccess.MyAppsService.RequiredAuthentication RequiredAuthentication { get; }
        byte[] ImageData { get; }
        bool IsLogsRetrievalEnabled { get; }
        System.Nullable<System.TimeSpan> InactivityTimeout { get; }
        bool IsMultiConfigApp { get; }
        bool LaunchExclusively { get; }
        bool IsPopup { get; }
        string RuntimeVersion { get; }
        string RuntimePath { get; }
        bool OneWindowPerApp { get; }
        bool Resizeable { get; }
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.ScrollBarMode ScrollBarMode { get; }
        bool UseADKWrapper { get; }
        int WindowWidth { get; }
        int WindowHeight { get; }
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web.BrowserTechnology BrowserTechnology { get; }
        bool TrackTimeout { get; }
        System.Nullable<System.TimeSpan> SessionTimeout { get; }
        WebAuthenticationType WebAuthenticationType { get; }
        ExpiredSsoCookieStrategy ExpiredSsoCookieStrategy { get; }
        bool WebAppPreloadEnabled { get; }
        bool ApplyDefaultLayoutOnLaunch { get; }
        bool ApplyDefaultSizeOnLaunch { get; }
        bool IsChecksumVerificationNecessary { get; }
        string DesktopShellEntryPointKey { get; }
        string DesktopShellEntryPointParameters { get; }
        string DesktopShellBundleAppKey { get; }
        bool SupportsWorkspaces { get; }
        BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.MagnetoWorkspaceDetails WorkspaceDetails { get; }
        BrariVan.Toolbar.DataAccess.AppInitialWindowState InitialWindowState { get; }
        string[] RelatedAppsKeys { get; }
        System.Collections.Generic.IEnumerable<BrariVan.Toolbar.DataAccess.MyAppsService.ISystemRequirementDto> SystemRequirements { get; }
        AppInteropDetails InteropDetails { get; }
        AppElectronDetails ElectronDetails { get; }
        System.Nullable<System.DateTimeOffset> LastUpdated { get; }
        /// <summary>
        /// Exposed as a List, so callers can add or remove entries even though the property has no
        /// setter.
        /// </summary>
        System.Collections.Generic.List<AppAttribute> Attributes { get; }
        AppRestrictions AppRestrictions { get; }
        bool EnableCloseConfirmation { get; }
        bool OmitAppmarketUrlParameter { get; }
        string[] SamlCookieDomains { get; }
        int Rank { get; }
        string LongName { get; set; }
        bool AnalyticInjection { get; set; }
        bool CidpSupported { get; set; }
        bool UsesBrandbar { get; set; }
    }
    /// <summary>
    /// Holds the app lists (all, my, favorite, featured) along with the sync state LastSyncDate and
    /// EntityTag. Changes are reported through two events and an observable. Initialized is a Task
    /// that callers can await before they read the lists.
    /// </summary>
    public interface IAppsCache
    {
        IToolbarApp[] AllApps { get; }
        IToolbarApp[] MyApps { get; }
        IToolbarApp[] FavoriteApps { get; }
        IToolbarApp FeaturedApp { get; }
        System.Nullable<System.DateTimeOffset> LastSyncDate { get; }
        string EntityTag { get; }
        System.Threading.Tasks.Task Initialized { get; }
        event System.Action Updated;
        event System.Action<IToolbarApp> UpdatedApp;
        System.IObservable<IToolbarApp[]> AppListUpdated { get; }
        /// <summary>
        /// Takes new details together with the sync date and entity tag to store. What the returned
        /// bool means is left to the implementer.
        /// </summary>
        bool Merge(IAppDetails[] newDetails, System.Nullable<System.DateTimeOffset> lastSyncDate, string entityTag);
        void LocalUpdatesSynchronized(IToolbarApp[] synchronizedApps);
        void ChangePosition(string appKey, int position);
        void AddToShortcuts(string appKey);
        void RemoveAndUninstallApp(string appKey);
        void ChangeDefaultLocationName(string appKey, string defaultLocationName);
        void AddCustomLocation(string appKey, string locationName, string locationUrl);
        void ModifyCustomLocation(string appKey, AppLocation location, string locationName, string locationUrl);
        void DeleteCustomLocation(string appKey, AppLocation location);
        void SetLaunchOnStartup(string appKey, bool appLaunchesOnStartup);
        /// <summary>
        /// Pairs with LocalUpdatesSynchronized, which receives the apps once they are synchronized.
        /// </summary>
        IToolbarApp[] GetLocalUpdates();
        /// <summary>
        /// The array elements are nullable, so any entry may be null.
        /// </summary>
        void FavoritesChanged(System.Nullable<int>[] appIdsOfFavoriteApps);
        void AppDeleted(string appKey);
        void AppAdded(string appKey);
        ILaunchable[] GetRelatedApplications(ILaunchable launchable);
        /// <summary>
        /// The generic forms require T to be a reference type implementing IToolbarApp, which lets
        /// GetAppOrNull&lt;T&gt; return null. What GetApp does when no app is found is left to the
        /// implementer.
        /// </summary>
        T GetAppOrNull<T>(string appKey) where T : class, IToolbarApp;
        IToolbarApp GetAppOrNull(string appKey);
        T GetApp<T>(string appKey) where T : class, IToolbarApp;
        IToolbarApp GetApp(string appKey);
    }
    /// <summary>
    /// None is 0, the value of an unset field.
    /// </summary>
    public enum StartupTokenKind
    {
        None = 0,
        SamlAssertion = 1,
        Composite = 2,
        SignedStartupToken = 3,
    }
    /// <summary>
    /// None is 0, so an unset field means no web authentication.
    /// </summary>
    public enum WebAuthenticationType
    {
        None = 0,
        ProvideWebSSOCookies = 1,
    }
}
