/*
 * Models an app that is launched from a Java package. The constructor keeps Java launch details
 * built from the runtime version and path in the app details. MapLocations joins the package
 * locations and the plain locations into one list and hands it to UpdateLocations along with the
 * default location name. The default package location is chosen from that list, and the reported
 * version is read from it. GetServerRepresentation sends only the custom locations back.
 */
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Model.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    public class PackagedJavaApp : ToolbarApp, IPackagedJavaApp
    {
        public PackagedJavaApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider) : base(baseDetails, toolbarDirectoriesProvider)
        {
            // The details are built once, from the runtime version and path present when the app
            // is created.
            JavaAppLaunchDetails = new JavaAppLaunchDetails(baseDetails.RuntimeVersion, baseDetails.RuntimePath);
        }

        protected override void MapLocations(IAppDetails baseDetails)
        {
            var packageLocations = baseDetails.PackageLocations;
            var locations = baseDetails.Locations;
            // Package locations come first in the merged array. Concat throws if either array is
            // null, so both must be present.
            var allLocations = packageLocations.Concat(locations).ToArray();
            UpdateLocations(baseDetails.DefaultLocationName, allLocations);
        }

        /// <summary>
        /// Returns the default location when it is a package location, otherwise the first package
        /// location, or null when there are none. Example: if the default is a plain location and
        /// PackageLocations is [A, B], the result is A.
        /// </summary>
        public IPackageLocation DefaultPackageLocation => DefaultLocation as IPackageLocation ?? PackageLocations.FirstOrDefault();

        /// <inheritdoc />
        public IPackageLocation[] PackageLocations => AppDetails.PackageLocations;

        /// <inheritdoc />
        public bool IsChecksumVerificationNecessary => AppDetails.IsChecksumVerificationNecessary;

        /// <inheritdoc />
        public override string Version => DefaultPackageLocation?.PackageVersion ?? base.Version;

        public override AppType Type => AppType.PackagedJava;

        public IJavaAppLaunchDetails JavaAppLaunchDetails { get; }

        public override ProgressType ProgressType => ProgressType.PackagedJavaLaunch;

        public override bool CanRepairApp => true;

        public override bool SupportCustomLocations => false;

        /// <inheritdoc />
        public override bool SupportsLaunchOnStartup => true;

        /// <inheritdoc />
        public override bool SupportsSecondaryLogin => true;

        /// <inheritdoc />
        public override IAppSettingsDto GetServerRepresentation()
        {
            // Cast throws InvalidCastException if any custom location does not implement
            // ILocationDto.
            var customLocationsDto = CustomLocations.Cast<ILocationDto>().ToArray();

            return new AppSettings(AppKey, Position, null, DefaultLocationName, LaunchOnStartup, customLocationsDto);
        }

        /// <inheritdoc />
        public override void Accept(ILaunchableVisitor visitor)
        {
            // Double dispatch: the visitor runs its overload for this concrete app type.
            visitor.Visit(this);
        }
    }
}
