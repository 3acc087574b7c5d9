/*
 * Installs a patch package on top of an existing installation. The output folder is wiped, the
 * package is extracted into it, and the manifest inside is loaded and deleted. Each manifest
 * instruction then builds one output file from the origin folder. The steps are awaited one after
 * another on the thread pool, because the manifest and patch files exist only after extraction. A
 * shared PatchProgressReporter maps extraction to the first half of the percentage range and
 * instruction processing to the second, while one statistics object times the whole run and each
 * phase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Diff;
using BrariVan.Toolbar.Foundation.Model.Installation.Instructions;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    internal class PatchInstaller : IPatchInstaller
    {
        private readonly IDiffAlgorithmFactory _diffAlgorithmFactory;
        private readonly ICompressionService _compressionService;
        private static readonly ILog Log = LogManager.GetLogger<PatchInstaller>();

        public PatchInstaller(IDiffAlgorithmFactory diffAlgorithmFactory, ICompressionService compressionService)
        {
            _diffAlgorithmFactory = diffAlgorithmFactory;
            _compressionService = compressionService;
        }

        /// <summary>
        /// If any step throws, the exception surfaces through the returned task and no statistics
        /// are returned.
        /// </summary>
        public async Task<IPackageInstallationStatistics> InstallAsync(string originDir, string outputDir, string packagePath, IProgress<int> progressPercent)
        {
            Argument.RequireNotNull(originDir, nameof(originDir));
            Argument.RequireNotNull(outputDir, nameof(outputDir));
            Argument.RequireNotNull(packagePath, nameof(packagePath));

            var statistics = new PackageInstallationStatistics();
            statistics.StartMeasureOverallInstallDuration();
            CleanOutputDirectory(outputDir);

            var progressReporter = new PatchProgressReporter(progressPercent);
            await UncompressPackage(packagePath, outputDir, statistics, progressReporter);
            var manifest = await LoadManifest(outputDir);
            await ProcessInstructions(manifest, originDir, outputDir, statistics, progressReporter);

            statistics.StopMeasureOverallInstallDuration();
            return statistics;
        }

        private static void CleanOutputDirectory(string output)
        {
            // we need to delete all files in output dir
            if (Directory.Exists(output))
                Directory.Delete(output, true);
        }

        private Task ProcessInstructions(Manifest manifest, string originDir, string outputDir, PackageInstallationStatistics statistics, PatchProgressReporter progress)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                var totalInstructions = manifest.TotalInstructions;
                Log.InfoFormat("Processing {0} manifest instructions...", totalInstructions);

                statistics.StartMeasurePatchingTime();

                // Both algorithms come from names in the manifest root. HashAlgorithm.Create
                // resolves a framework algorithm name such as SHA256.
                var hashAlgorithm = HashAlgorithm.Create(manifest.HashAlgorithm);
                var diffAlgorithm = _diffAlgorithmFactory.Create(manifest.DiffAlgorithm);

                var instructions = manifest.GetInstructions(hashAlgorithm, diffAlgorithm);

                var count = 0;
                foreach (var it in instructions)
                {
                    // A failing instruction is logged with its ToString (type, path and expected
                    // hash) and rethrown. This stops the remaining instructions and leaves the
                    // patching timer running.
                    try
                    {
                        it.Execute(originDir, outputDir);
                    }
                    catch (Exception e)
                    {
                        Log.Error(string.Format("An error occurred while process instruction {{{0}}}", it), e);
                        throw;
                    }
                    // Progress is reported after each instruction completes. With 4 instructions,
                    // the third lands at 50 + 37 = 87 percent.
                    progress.ReportProgressManifestInstructions(++count, totalInstructions);
                }

                statistics.StopMeasurePatchingTime();

            }, CancellationToken.None);
        }

        private Task UncompressPackage(string packagePath, string output, PackageInstallationStatistics statistics, PatchProgressReporter progressReporter)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.Info("Extracting files from package...");

                statistics.StartMeasureDecompressionTime();

                // Extraction progress passes processed and total bytes cast to int. Zero-total
                // updates are skipped, which keeps the reporter from dividing by a zero total.
                _compressionService.DecompressDirectory(packagePath, output, args =>
                {
                    if (args.TotalBytes != 0)
                        progressReporter.ReportProgressExtract((int) args.ProcessedBytes, (int) args.TotalBytes);
                });

                statistics.StopMeasureDecompressionTime();

                Log.InfoFormat("Files extracted from package in {0}ms.", (int) statistics.ElapsedTimeDecompressing.TotalMilliseconds);
            }, CancellationToken.None);
        }

        private Task<Manifest> LoadManifest(string outputDir)
        {
            Argument.RequireNotNull(outputDir, nameof(outputDir));

            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                // The package must contain this manifest at its root. After extraction it sits
                // directly in the output folder.
                var manifestPath = Path.Combine(outputDir, "InstallationManifest.Toolbar.xml");
                Log.InfoFormat("Loading manifest from {0}...", manifestPath);

                var manifest = new Manifest(manifestPath);

                Log.Info("Loaded manifest, deleting manifest file...");

                // Manifest reads the whole document into memory, so the file can be removed now
                // and does not stay in the installed output.
                File.Delete(manifestPath);

                return manifest;
            }, CancellationToken.None);
        }
    }
}
