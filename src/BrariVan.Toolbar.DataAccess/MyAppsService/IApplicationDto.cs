/*
 * Describes one application as a read-only bundle of detail objects: its image, entry point,
 * package locations, per-technology details for web, Java, .NET, interop and Electron, and its
 * system requirements. IsChecksumVerificationNecessary is the only member with a setter, so it is
 * the one value a consumer can change after the object is read.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IApplicationDto
    {
        string MoreInfoUrl { get; }
        bool UseADKWrapper { get; }
        bool IsChecksumVerificationNecessary { get; set; }

        IImageDto Image { get; }
        IDesktopShellEntryPointDto DesktopShellEntryPoint { get; }
        IAppDesktopShellBundleDto DesktopShellBundleDetails { get; }
        IPackageLocationDto[] PackageLocations { get; }
        IAppBrandbarDto BrandBarDetails { get; }
        IAppGeneralDto GeneralDetails { get; }
        IAppAppearanceDto Appearance { get; }
        IAppWebDto WebDetails { get; }
        IAppJavaDto JavaDetails { get; }
        IAppDotNetDto DotNetDetails { get; }
        IAppInteropDto InteropDetails { get; }
        IAppElectronDto ElectronDetails { get; }
        IEnumerable<ISystemRequirementDto> SystemRequirements { get; }
        /// <summary>
        /// Nullable, so an application may carry no update time.
        /// </summary>
        System.DateTimeOffset? LastUpdated { get; }
    }
}
