/*
 * Installs a package into an output directory while reporting percent progress. It returns
 * statistics on start time, total time, and time spent decompressing and patching.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    public interface IPackageInstallationStatistics
    {
        DateTimeOffset StartTime { get; }
        TimeSpan TotalInstallationTime { get; }
        TimeSpan ElapsedTimeDecompressing { get; }
        TimeSpan ElapsedTimePatching { get; }

    }

    public interface IPackageInstaller
    {
        Task<IPackageInstallationStatistics> InstallAsync(string outputDir, string packagePath, IProgress<int> progressPercentage);
    }
}
