/*
 * Installs a package from an origin directory into an output directory and returns the same
 * statistics.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    public interface IPatchInstaller
    {
        Task<IPackageInstallationStatistics> InstallAsync(string originDir, string outputDir, string packagePath, IProgress<int> progressPercentage);
    }
}
