/*
 * Declares overloads that build OnlinePackageInfo from whatever names a package: a launch message,
 * a packaged app with an optional location, an app key, a PackageIdentifier, or an app key with an
 * explicit version.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;

public interface IOnlinePackageInfoFactory
{
    OnlinePackageInfo Create(IPackagedAppLaunchMessage launchMessage);
    OnlinePackageInfo Create(IPackagedApp packagedApp);
    OnlinePackageInfo Create(IPackagedApp packagedApp, IPackageLocation specificPackageLocation);
    OnlinePackageInfo Create(string appKey, IPackageLocation specificPackageLocation);
    OnlinePackageInfo Create(PackageIdentifier packageIdentifier);
    OnlinePackageInfo Create(string appKey);
    /// <summary>
    /// specificPath defaults to null, so a caller may pin a version without giving a path.
    /// </summary>
    OnlinePackageInfo Create(string appKey, string specificVersion, string specificPath = null);
}
