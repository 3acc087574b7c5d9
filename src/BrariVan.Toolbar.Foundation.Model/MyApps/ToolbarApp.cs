/*
 * Models a toolbar application on top of an IAppDetails snapshot. Most properties read straight
 * through to AppDetails, but the constructor copies out the launch permission, position, hide
 * flag, launch-on-startup flag, locations and attributes, and these copies are then changed
 * through the explicit IModifiableToolbarApp members. MapDetails runs from the constructor and
 * ends by calling MapLocations, which stores the location array and resolves DefaultLocation by
 * name through GetDefaultLocation. Every location edit swaps or rewrites the Locations array and
 * keeps DefaultLocation in step. Derived classes supply the app type, the capability flags, the
 * visitor dispatch and the progress type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    // ReSharper disable once ClassTooBig
    public abstract class ToolbarApp : IModifiableToolbarApp
    {
        /// <summary>
        /// Used only by LogDirectory, to turn the app key into a log folder path.
        /// </summary>
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        /// <summary>
        /// Starts as AppDetails.HideFromMyApps, is cleared by SetVisibleInMyApps, and is read by
        /// IsVisibleInMyApps.
        /// </summary>
        private bool _hideFromMyApps;
        /// <summary>
        /// Raw stored flag; the public LaunchOnStartup also requires SupportsLaunchOnStartup.
        /// </summary>
        private bool _launchOnStartup;

        public IAppDetails AppDetails { get; private set; }

        /// <summary>
        /// True only when the details mark the app multi-config and it does not have exactly one
        /// predefined location, e.g. 0 or 2 predefined locations give true and 1 gives false.
        /// </summary>
        public bool IsMultiConfigApp
        {
            get { return AppDetails.IsMultiConfigApp && PredefinedLocations.Length != 1; }
        }

        public bool LaunchExclusively
        {
            get { return AppDetails.LaunchExclusively; }
        }

        public AppRestrictions AppRestrictions
        {
            get { return AppDetails.AppRestrictions; }
        }

        public int Rank
        {
            get { return AppDetails.Rank; }
        }

        /// <summary>
        /// Sends back the key, position, default location name and startup flag, plus the editable
        /// locations only; predefined locations are left out and the fourth argument is passed as
        /// null.
        /// </summary>
        public virtual IAppSettingsDto GetServerRepresentation()
        {
            var customLocations = CustomLocations.Cast<ILocationDto>().ToArray();
            return new AppSettings(AppKey, Position, DefaultLocationName, null, LaunchOnStartup, customLocations);
        }

        /// <summary>
        /// Reduces to the predefined location with the lowest Order, keeping x unless y is strictly
        /// lower, so the earlier one wins a tie; e.g. Orders 2, 0, 1 pick the one with 0. Returns
        /// an empty string when no predefined location exists.
        /// </summary>
        public virtual string GetDefaultUrlForCustomLocation()
        {
            var predefinedLocations = PredefinedLocations;
            return predefinedLocations.Any() ? predefinedLocations.Aggregate(delegate(AppLocation x, AppLocation y)
            {
                return x.Order < y.Order ? x : y;
            }).Url : string.Empty;
        }

        public int AppId { get { return AppDetails.AppId; } }

        public string Name { get { return AppDetails.Name; } }
        public string LongName { get { return AppDetails.LongName; } }

        public string AppKey { get { return AppDetails.AppKey; } }

        public string DisplayName { get { return AppDetails.DisplayName; } }

        public string Description { get { return AppDetails.Description; } }

        public string Keywords { get { return AppDetails.Keywords; } }

        public string MoreInfoUrl { get { return AppDetails.MoreInfoUrl; } }

        public bool AllowView { get { return AppDetails.AllowView; } }

        public bool IsBrowsable { get { return AppDetails.IsBrowsable; } }

        public bool CanRunWithoutWebSso { get { return AppDetails.CanRunWithoutWebSso; } }

        public DateTimeOffset? LastLoginTime { get { return AppDetails.LastLoginTime; } }

        public DateTimeOffset? LastUpdated { get { return AppDetails.LastUpdated; } }

        public bool ShowLastLoginTime { get { return AppDetails.ShowLastLoginTime; } }

        public StartupTokenDetails StartupTokenDetails { get { return AppDetails.StartupTokenDetails; } }

        public bool SkipAppTracking
        {
            // Exposes the details' IsDetachedFromToolbar value under the tracking name.
            get { return AppDetails.IsDetachedFromToolbar; }
        }

        public RequiredAuthentication RequiredAuthentication
        {
            get { return AppDetails.RequiredAuthentication; }
        }

        public abstract bool SupportCustomLocations { get; }

        public abstract bool SupportsLaunchOnStartup { get; }

        public abstract bool SupportsSecondaryLogin { get; }

        public abstract bool CanRepairApp { get; }

        public string[] PluginAppKeys
        {
            get { return AppDetails.PluginAppKeys; }
        }

        public string[] RealtedApplicationKeys
        {
            get { return AppDetails.RelatedAppsKeys; }
        }

        public IEnumerable<ISystemRequirementDto> SystemRequirements
        {
            get { return AppDetails.SystemRequirements; }
        }

        public AppInteropDetails InteropDetails
        {
            get { return AppDetails.InteropDetails; }
        }

        public TimeSpan? InactivityTimeout
        {
            get { return AppDetails.InactivityTimeout; }
        }

        public virtual bool SkipSplashScreen
        {
            get { return AppDetails.SkipSplashScreen; }
        }

        public bool CidpSupported
        {
            get { return AppDetails.CidpSupported; }
        }

        public bool AllowLaunch { get; private set; }
        public LaunchRestrictionReason? LaunchRestrictionReason { get; private set; }

        /// <summary>
        /// A startup app that is not browsable counts as a desktop service; LaunchOnStartup already
        /// folds in SupportsLaunchOnStartup.
        /// </summary>
        public bool IsDesktopService
        {
            get
            {
                return LaunchOnStartup && !IsBrowsable;
            }
        }

        public bool IsEmbeddedApp
        {
            get
            {
                // Covers everything IsToolbarComponent covers, plus the APP0 key.
                return IsDesktopService || AppKey == "APP0" || AppKey == "ChromiumHost" || AppKey == "MagnetoWeb" || AppKey == "PlexusBroker";
            }
        }

        public bool IsToolbarComponent
        {
            get
            {
                return IsDesktopService || AppKey == "ChromiumHost" || AppKey == "MagnetoWeb" || AppKey == "PlexusBroker";
            }
        }

        public bool IsAttachedApp
        {
            get
            {
                // Every embedded app is attached, plus a few fixed keys and any app whose type is
                // DesktopShellBundle.
                return IsEmbeddedApp || AppKey == "ElectronNotifier" || AppKey == "PlexusBroker" || AppKey == "Pandora" || Type == AppType.DesktopShellBundle;
            }
        }

        public bool IsLogsRetrievalEnabled
        {
            get { return AppDetails.IsLogsRetrievalEnabled; }
        }

        public byte[] ImageData
        {
            get { return AppDetails.ImageData; }
        }

        public bool IsFeatured
        {
            get { return AppDetails.IsFeatured; }
        }

        /// <summary>
        /// Starts from the details and is changed by SetPosition and SetVisibleInMyApps; -1 hides
        /// the app from My Apps, and 1 to 5 make a browsable app a shortcut.
        /// </summary>
        public int Position { get; private set; }

        public string DefaultLocationName { get { return DefaultLocation?.Name; } }

        public bool LaunchOnStartup
        {
            get
            {
                return SupportsLaunchOnStartup && _launchOnStartup;
            }
        }

        /// <summary>
        /// Starts as an empty array rather than null. Most edits replace it whole, but
        /// ModifyCustomLocation writes into the current array in place.
        /// </summary>
        public virtual AppLocation[] Locations { get; protected set; } = new AppLocation[0];

        /// <summary>
        /// Filters again on every read, so each access builds a new array; callers reading it in a
        /// loop pay for this each time.
        /// </summary>
        public AppLocation[] PredefinedLocations
        {
            get { return Locations.Where(x => !x.IsEditable).ToArray(); }
        }

        public AppLocation[] CustomLocations
        {
            get { return Locations.Where(x => x.IsEditable).ToArray(); }
        }

        public bool IsWebApp
        {
            get { return Type == AppType.Web; }
        }

        public virtual string Version
        {
            get
            {
                // Takes the first non-null value from three sources in order: the package version
                // when the default location is a PackageLocation, then the default location's
                // LinkedAppVersion, then AppDetails.Version.
                var version = DefaultLocation is PackageLocation ? ((PackageLocation)DefaultLocation).PackageVersion : null;

                return version ?? (DefaultLocation == null ? null : DefaultLocation.LinkedAppVersion) ?? AppDetails.Version;
            }
        }

        public bool IsShortcut
        {
            get
            {
                // Only positions 1 through 5 count, and only for browsable apps; positions 0 and 6
                // are not shortcuts.
                return Position > 0 && Position <= 5 && IsBrowsable;
            }
        }

        public bool IsFavorite
        {
            get
            {
                return IsVisibleInMyApps;
            }
        }

        public bool IsVisibleInMyApps
        {
            get
            {
                // Hidden when the position is -1, when the app is not browsable, or when the hide
                // flag is set; other negative positions still count as visible.
                return Position != -1 && IsBrowsable && !_hideFromMyApps;
            }
        }

        public AppLocation GetLocation(string locationName)
        {
            // A null or empty name returns DefaultLocation, while a name that matches nothing
            // returns null.
            return !string.IsNullOrEmpty(locationName) ? Locations.FirstOrDefault(appLocation => appLocation.Name == locationName) : DefaultLocation;
        }

        /// <summary>
        /// MapDetails calls the virtual MapLocations and SetDefaultLocation, so overrides in
        /// derived classes run before the derived constructor body.
        /// </summary>
        protected ToolbarApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            MapDetails(baseDetails);
        }

        void IModifiableToolbarApp.SetLaunchOnStartup(bool appLaunchesOnStartup)
        {
            _launchOnStartup = appLaunchesOnStartup;
        }

        void IModifiableToolbarApp.SetPosition(int position)
        {
            Position = position;
        }

        public void SetVisibleInMyApps()
        {
            // Moves a negative position such as -1 up to 0 so the app becomes visible, leaves a
            // positive position unchanged, and clears the hide flag.
            Position = Position < 0 ? 0 : Position;
            _hideFromMyApps = false;
        }

        void IModifiableToolbarApp.AddCustomLocation(string locationName, string locationUrl)
        {
            // Names must be unique across all locations, predefined ones included.
            if (Locations.Any(x => x.Name == locationName))
            {
                throw new InvalidOperationException("Location name is already used in application");
            }
            // The new editable location takes the current count as its Order, e.g. with 3 existing
            // locations it gets Order 3, and it is appended to a new array.
            var newLocation = new AppLocation(locationName, locationUrl, Locations.Length, true);
            Locations = Locations.Concat(new[] { newLocation }).ToArray();
        }

        void IModifiableToolbarApp.ModifyCustomLocation(AppLocation location, string locationName, string locationUrl)
        {
            // The replacement keeps the old Order. Replace writes it into the current array by
            // reference match and does nothing if the old location is absent. DefaultLocation is
            // then moved to the new object when it was the replaced one.
            var newLocation = new AppLocation(locationName, locationUrl, location.Order, true);
            var locations = Locations;
            Replace(locations, location, newLocation);
            Locations = locations;

            if (ReferenceEquals(DefaultLocation, location))
            {
                DefaultLocation = newLocation;
            }
        }

        void IModifiableToolbarApp.DeleteCustomLocation(AppLocation location)
        {
            var itemToExcept = new[] { location };
            // Except returns distinct elements of the new array. Afterwards the default is
            // resolved again by its old name, so deleting the default location sends
            // GetDefaultLocation down its fallback path.
            Locations = Locations.Except(itemToExcept).ToArray();
            SetDefaultLocation(DefaultLocationName);
        }

        void IModifiableToolbarApp.RestrictLaunch(LaunchRestrictionReason reason)
        {
            // Launch can only be switched off here; after construction nothing in this class sets
            // AllowLaunch back to true. A later call overwrites the earlier reason.
            AllowLaunch = false;
            LaunchRestrictionReason = reason;
        }

        /// <summary>
        /// Changes the passed array in place, which is why ModifyCustomLocation can assign the same
        /// array back.
        /// </summary>
        private static void Replace(AppLocation[] locations, AppLocation location, AppLocation newLocation)
        {
            var index = Array.IndexOf(locations, location);
            if (index != -1)
            {
                locations[index] = newLocation;
            }
        }

        void IModifiableToolbarApp.SetDefaultLocationName(string newDefaultLocationName)
        {
            SetDefaultLocation(newDefaultLocationName);
        }

        protected void UpdateLocations(string newDefaultLocationName, AppLocation[] locations)
        {
            // Locations must be assigned before SetDefaultLocation, because the default is
            // searched for in them.
            Locations = locations;
            SetDefaultLocation(newDefaultLocationName);
        }

        protected virtual void SetDefaultLocation(string defaultLocationName)
        {
            DefaultLocation = GetDefaultLocation(defaultLocationName);
        }

        private void MapDetails(IAppDetails baseDetails)
        {
            // The mutable state is copied into this object's own fields, so later changes through
            // IModifiableToolbarApp do not go back into AppDetails. Attributes is assigned only
            // after the locations are mapped.
            AppDetails = baseDetails;

            _hideFromMyApps = baseDetails.HideFromMyApps;
            AllowLaunch = baseDetails.AllowLaunch;
            Position = baseDetails.Position;
            _launchOnStartup = baseDetails.LaunchOnStartup;

            MapLocations(baseDetails);
            Attributes = baseDetails.Attributes;
        }

        protected virtual void MapLocations(IAppDetails baseDetails)
        {
            UpdateLocations(baseDetails.DefaultLocationName, baseDetails.Locations);
        }

        public string LogDirectory
        {
            get
            {
                var appKey = AppKey;
                // When AppKey is null or empty, the numeric AppId in invariant culture is used
                // instead, e.g. id 42 gives the key "42". A warning is logged on every read that
                // falls back.
                if (string.IsNullOrEmpty(appKey))
                {
                    Log.WarnFormat("AppKey was not defined for application {0}, Key '{1}' will be used instead for log directory name",
                        Name, AppId);
                    appKey = AppId.ToString(CultureInfo.InvariantCulture);
                }

                return _toolbarDirectoriesProvider.GetAppLogDirectory(appKey);
            }
        }

        /// <summary>
        /// Set only through SetDefaultLocation and ModifyCustomLocation; null when there are no
        /// locations or no fallback applies.
        /// </summary>
        public AppLocation DefaultLocation { get; private set; }

        /// <summary>
        /// Resolves in this order: an exact name match; otherwise the only location when there is
        /// just one; otherwise, for a multi-config app, no default (null); otherwise the first
        /// location, with a warning. E.g. three locations, name "Prod" not found, not multi-config,
        /// gives the first location.
        /// </summary>
        private AppLocation GetDefaultLocation(string defaultLocationName)
        {
            if (Locations.Length == 0)
            {
                Log.Warn(string.Format("App {0} has no location defined, it will not be possible to launch this application.", this));
                return null;
            }

            var location = Locations.FirstOrDefault(l => l.Name == defaultLocationName);

            if (location != null)
            {
                return location;
            }

            // A null name is the ordinary no-default case, so only a named miss is logged.
            if (defaultLocationName != null)
            {
                Log.Info(string.Format("App {0} - location {1} not found. IsMultiConfigApp: {2}, PredefinedLocations: {3}", this, defaultLocationName, AppDetails.IsMultiConfigApp, PredefinedLocations.Length));
            }

            if (Locations.Length == 1)
            {
                location = Locations[0];
            }
            else if (IsMultiConfigApp)
            {
                if (PredefinedLocations.Length == 1)
                {
                    location = PredefinedLocations.First();
                }
            }
            else
            {
                location = Locations.First();
                Log.Warn(string.Format("App {0} has no default location set, first location '{1}' will be used instead", this, location.Name));
            }

            return location;
        }

        public virtual bool IsSingleWindow
        {
            get { return AppDetails.OneWindowPerApp; }
        }

        /// <summary>
        /// Publicly settable, and initialised from the details at construction.
        /// </summary>
        public List<AppAttribute> Attributes { get; set; }

        public override string ToString()
        {
            return $"[Name: {Name}, AppKey: {AppKey}, Id: {AppId}, Type: {Type}]";
        }

        private static readonly ILog Log = LogManager.GetLogger<ToolbarApp>();

        public abstract AppType Type { get; }

        public abstract void Accept(ILaunchableVisitor visitor);

        public abstract ProgressType ProgressType { get; }
    }
}
