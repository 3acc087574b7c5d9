/*
 * Models a toolbar app launched as a desktop shell bundle. Its version, metadata and default
 * location all come from the package locations in the app details, and each falls back to a
 * default when no package location exists. Visitors dispatch on it through Accept, and its server
 * representation sends only the key, position, default location name and startup flag.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using System;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    public class MagnetoBundleApp: ToolbarApp, IMagnetoBundleApp
    {
        public MagnetoBundleApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider) : base(baseDetails, toolbarDirectoriesProvider)
        {
        }

        public string Metadata => DefaultPackageLocation?.Metadata ?? String.Empty;

        /// <summary>
        /// Uses the default location only when it is a PackageLocation, otherwise the first package
        /// location, and gives null when there are none. A null PackageLocations array makes
        /// FirstOrDefault throw.
        /// </summary>
        public IPackageLocation DefaultPackageLocation => DefaultLocation as PackageLocation ?? PackageLocations.FirstOrDefault();

        public IPackageLocation[] PackageLocations => AppDetails.PackageLocations;

        public bool IsChecksumVerificationNecessary => AppDetails.IsChecksumVerificationNecessary;

        /// <summary>
        /// A package version wins over the base version, which is used only when no package
        /// location exists.
        /// </summary>
        public override string Version => DefaultPackageLocation?.PackageVersion ?? base.Version;
        public override AppType Type => AppType.DesktopShellBundle;
        public override ProgressType ProgressType => ProgressType.DesktopShellAppLaunch;
        public override bool CanRepairApp => false;
        public override bool SupportCustomLocations => false;
        public override bool SupportsLaunchOnStartup => true;

        public override bool SupportsSecondaryLogin => true;

        public override IAppSettingsDto GetServerRepresentation()
        {
            return new AppSettings(AppKey, Position,null, DefaultLocationName, LaunchOnStartup, null);
        }

        public override void Accept(ILaunchableVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override void MapLocations(IAppDetails baseDetails)
        {
            // Every package location must be an AppLocation, or Cast throws InvalidCastException
            // while the locations are mapped.
            UpdateLocations(baseDetails.DefaultLocationName, baseDetails.PackageLocations.Cast<AppLocation>().ToArray());
        }
    }
}
