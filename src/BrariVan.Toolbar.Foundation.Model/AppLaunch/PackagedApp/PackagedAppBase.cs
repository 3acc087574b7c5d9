using System.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp
{
    /// <summary>
    /// An app delivered as a package (.NET, Electron): its locations are its package locations,
    /// and its version is the default package's.
    /// </summary>
    public abstract class PackagedAppBase : ToolbarApp, IPackagedApp
    {
        protected PackagedAppBase(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
            : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        /// <summary>
        /// Falls back to the first package location when the default is not a package location.
        /// </summary>
        public IPackageLocation DefaultPackageLocation => DefaultLocation as IPackageLocation ?? PackageLocations.FirstOrDefault();

        public IPackageLocation[] PackageLocations => AppDetails.PackageLocations;

        public bool IsChecksumVerificationNecessary => AppDetails.IsChecksumVerificationNecessary;

        public override string Version => DefaultPackageLocation?.PackageVersion ?? base.Version;

        public override bool CanRepairApp => true;

        public override bool SupportCustomLocations => false;

        public override bool SupportsLaunchOnStartup => true;

        public override bool SupportsSecondaryLogin => true;

        public override IAppSettingsDto GetServerRepresentation()
        {
            return new AppSettings(AppKey, Position, null, DefaultLocationName, LaunchOnStartup, null);
        }

        protected override void MapLocations(IAppDetails baseDetails)
        {
            UpdateLocations(baseDetails.DefaultLocationName, baseDetails.PackageLocations.Cast<AppLocation>().ToArray());
        }
    }
}
