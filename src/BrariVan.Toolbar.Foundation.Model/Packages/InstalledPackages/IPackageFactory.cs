/*
 * Internal factory that builds an IPackage from identity values; installationDirectory is
 * optional.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;

internal interface IPackageFactory
{
    IPackage Create(string appKey, string locationName, string version, string installationDirectory = null);
}
