/*
 * Installs a full package by decompressing it into the output folder on the thread pool while
 * timing the work. InstallAsync checks its arguments, starts the overall timer, awaits the
 * extraction and returns the filled statistics. ExtractPackage times decompression separately and
 * forwards the compression service's percentage straight to the caller's progress.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    internal class PackageInstaller : IPackageInstaller
    {
        private static readonly ILog Log = LogManager.GetLogger<PackageInstaller>();

        private readonly ICompressionService _compressionService;

        public PackageInstaller(ICompressionService compressionService)
        {
            _compressionService = compressionService;
        }

        public async Task<IPackageInstallationStatistics> InstallAsync(string outputDir, string packagePath, IProgress<int> progressPercentage)
        {
            Argument.RequireNotNull(outputDir, nameof(outputDir));
            Argument.RequireNotNull(packagePath, nameof(packagePath));

            var statistics = new PackageInstallationStatistics();
            statistics.StartMeasureOverallInstallDuration();
            await ExtractPackage(packagePath, outputDir, statistics, progressPercentage);
            statistics.StopMeasureOverallInstallDuration();

            // Overall time is logged as whole milliseconds, truncated by the int cast.
            Log.InfoFormat("Package installed in {0}ms.", (int) statistics.TotalInstallationTime.TotalMilliseconds);

            return statistics;
        }

        private Task ExtractPackage(string packagePath, string outputDir, PackageInstallationStatistics packageInstallationStatistics, IProgress<int> progressPercentage)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.InfoFormat("Decompressing package {0} to {1}...", packagePath, outputDir);

                packageInstallationStatistics.StartMeasureDecompressionTime();

                // Creates the output folder if needed. Existing files there are left in place.
                Directory.CreateDirectory(outputDir);
                _compressionService.DecompressDirectory(packagePath, outputDir, (CompressionProgressArgs args) =>
                {
                    // Updates with a zero total are dropped. Any other update calls Report
                    // directly, so a progress object is needed whenever such an update arrives.
                    if (args.TotalBytes != 0)
                        progressPercentage.Report(args.Percentage);
                });

                packageInstallationStatistics.StopMeasureDecompressionTime();

                Log.InfoFormat("Package decompressed in {0}ms", (int) packageInstallationStatistics.ElapsedTimeDecompressing.TotalMilliseconds);
            }, CancellationToken.None);
        }
    }
}
