/*
 * Declares installed-package lookups: a collection for each app key, or one package and an
 * existence check by key, location name and version.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;

public interface IInstalledPackagesRegistry
{
    InstalledPackageCollection GetInstalledPackages(string appKey);
    IPackage GetInstalledPackage(string appKey, string locationName, string version);
    bool IsPackageInstalled(string appKey, string locationName, string version);
}
