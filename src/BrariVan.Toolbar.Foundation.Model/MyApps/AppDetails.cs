/*
 * Holds one app's settings as a plain mutable record behind IAppDetails. These cover identity,
 * launch and window options, web authentication, packaging, workspace and interop details. Every
 * member is a read-write auto-property except two: SystemRequirements turns a null backing value
 * into an empty sequence, and ToString formats a short label for logs. No member validates its
 * value or depends on another, so callers can fill and read them in any order.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    /// <summary>
    /// With no access modifier the class is internal to its assembly, so code elsewhere reaches
    /// these values only through IAppDetails.
    /// </summary>
    class AppDetails : IAppDetails
    {
        /// <summary>
        /// Backing store for SystemRequirements; it stays null until assigned and may be set back
        /// to null, which the getter hides from readers.
        /// </summary>
        private IEnumerable<ISystemRequirementDto> _systemRequirements;

        public int AppId { get; set; }

        public AppType AppType { get; set; }

        public string Name { get; set; }

        public string LongName { get; set; }

        public string DisplayName { get; set; }

        public string AppKey { get; set; }

        public string Description { get; set; }

        public string Keywords { get; set; }

        public string MoreInfoUrl { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Reference-typed properties such as these arrays have no initializer, so they read as
        /// null until a caller assigns them.
        /// </summary>
        public AppLocation[] Locations { get; set; }

        public PackageLocation[] PackageLocations { get; set; }

        public string[] PluginAppKeys { get; set; }

        public bool LaunchOnStartup { get; set; }

        public int Position { get; set; }

        public string DefaultLocationName { get; set; }

        public bool IsFeatured { get; set; }

        public bool HideFromMyApps { get; set; }

        public bool IsBrowsable { get; set; }

        public bool IsDetachedFromToolbar { get; set; }

        /// <summary>
        /// Nullable, so an unset timeout can be told apart from a zero TimeSpan; the same holds for
        /// SessionTimeout, LastLoginTime and LastUpdated.
        /// </summary>
        public TimeSpan? InactivityTimeout { get; set; }        

        public bool IsMultiConfigApp { get; set; }
        public bool LaunchExclusively { get; set; }

        public bool IsPopup { get; set; }

        public bool IsLogsRetrievalEnabled { get; set; }

        public string RuntimeVersion { get; set; }
        public string RuntimePath { get; set; }

        public bool OneWindowPerApp { get; set; }

        public bool Resizeable { get; set; }
        public ScrollBarMode ScrollBarMode { get; set; }

        public bool UseADKWrapper { get; set; }

        public int WindowWidth { get; set; }

        public int WindowHeight { get; set; }
        public BrowserTechnology BrowserTechnology { get; set; }

        public bool TrackTimeout { get; set; }

        public bool AnalyticInjection { get; set; }

        public TimeSpan? SessionTimeout { get; set; }

        public WebAuthenticationType WebAuthenticationType { get; set; }

        public ExpiredSsoCookieStrategy ExpiredSsoCookieStrategy { get; set; }

        public bool WebAppPreloadEnabled { get; set; }

        public bool ApplyDefaultLayoutOnLaunch { get; set; }

        public bool ApplyDefaultSizeOnLaunch { get; set; }

        public bool IsChecksumVerificationNecessary { get; set; }

        public bool AllowLaunch { get; set; }

        public bool AllowView { get; set; }

        public DateTimeOffset? LastLoginTime { get; set; }

        public bool ShowLastLoginTime { get; set; }

        public byte[] ImageData { get; set; }

        public bool SkipSplashScreen { get; set; }

        public bool CanRunWithoutWebSso { get; set; }

        public StartupTokenDetails StartupTokenDetails { get; set; }
        public RequiredAuthentication RequiredAuthentication { get; set; }

        public string DesktopShellEntryPointKey { get; set; }
        public string DesktopShellEntryPointParameters { get; set; }

        public string DesktopShellBundleAppKey { get; set; }
        public string[] DesktopShellBundleEntryPointAppKeys { get; set; }

        public bool SupportsWorkspaces { get; set; }
        public MagnetoWorkspaceDetails WorkspaceDetails { get; set; }
        public string[] RelatedAppsKeys { get; set; }

        public IEnumerable<ISystemRequirementDto> SystemRequirements
        {
            get
            {
                // Readers can enumerate without a null check, because an unassigned or
                // null-assigned value yields an empty sequence instead.
                return _systemRequirements ?? Enumerable.Empty<ISystemRequirementDto>();
            }
            set
            {
                _systemRequirements = value;
            }
        }
        public AppInteropDetails InteropDetails { get; set; }
        public AppElectronDetails ElectronDetails { get; set; }
        public AppInitialWindowState InitialWindowState { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }

        /// <summary>
        /// Like the arrays above, the list is null until set; it is not created on construction.
        /// </summary>
        public List<AppAttribute> Attributes { get; set; }

        public AppRestrictions AppRestrictions { get; set; }

        public bool EnableCloseConfirmation { get; set; }

        public bool OmitAppmarketUrlParameter { get; set; }

        public string[] SamlCookieDomains { get; set; }

        public int Rank { get; set; }

        public bool CidpSupported { get; set; }

        public bool UsesBrandbar { get; set; }

        public override string ToString()
        {
            // For Name "Mail" and AppId 42 this gives "[Name: Mail, Id: 42, Type: ...]" with the
            // AppType member name after Type; a null Name leaves an empty gap, since string.Format
            // writes null arguments as empty text.
            return string.Format("[Name: {0}, Id: {1}, Type: {2}]", this.Name, this.AppId, this.AppType);
        }
    }
}
