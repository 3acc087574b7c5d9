/*
 * Declares async cleanup of installed packages, for all apps or for one app key.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;

public interface IInstalledPackagesCleanupService
{
    Task CleanupAllAppPackages();
    Task CleanupAppPackages(string appKey);
}
