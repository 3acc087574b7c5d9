/*
 * Pre-downloads the packages a new manifest lists for preloading, in order of bitness preference,
 * through one downloader created per call. If one of those packages is the toolbar at a version
 * other than the running one, its installed files are copied into the new execution directory. The
 * outcome becomes a ToolbarRestartSettings saying whether the next start should use that
 * directory. A failure in one package is logged and the loop moves on; only cancellation of the
 * caller's token stops the run.
 */
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Packages;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal sealed class BackgroundUpdateDownloader : IBackgroundUpdateDownloader
{
    public BackgroundUpdateDownloader(Func<IBackgroundPackageDownloader> backgroundPackageDownloaderFactory, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IToolbarVersionProvider toolbarVersionProvider, IFileSystem fileSystem, ICommandLineArguments commandLineArguments)
    {
        _backgroundPackageDownloaderFactory = backgroundPackageDownloaderFactory;
        _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        _toolbarVersionProvider = toolbarVersionProvider;
        _fileSystem = fileSystem;
        _commandLineArguments = commandLineArguments;
    }

    public async Task<ToolbarRestartSettings> DownloadUpdate(IToolbarComponentManifestDto newManifest, CancellationToken cancellationToken = default)
    {
        Log.InfoFormat("Download background update defined in manifest version {0}", newManifest.Version);

        var backgroundPackageDownloader = _backgroundPackageDownloaderFactory();

        string? newToolbarVersion = null;
        var packages = newManifest.UpdatePreloadInfo?.PackagesToPreload ?? Enumerable.Empty<IToolbarUpdatePreloadPackageDto>();
        // Example on a 64-bit system: versions "5.1" and "5.1_x64" are ordered "5.1_x64" first,
        // and on a 32-bit system "5.1" comes first. A package with no version gets the lower key
        // on either system.
        foreach (var packageDto in packages.OrderByDescending(dto => Environment.Is64BitOperatingSystem ? dto.Version?.EndsWith("_x64", StringComparison.InvariantCultureIgnoreCase) ?? false : dto.Version?.EndsWith("_x64", StringComparison.InvariantCultureIgnoreCase) == false)) // first download the suitable bitness package
        {
            try
            {
                Log.InfoFormat("Pre-loading package appKey={0}, version={1}", packageDto.AppKey, packageDto.Version);
                
                var package = await backgroundPackageDownloader.GetOrDownloadPackage(packageDto.AppKey, packageDto.Version, cancellationToken).ConfigureAwait(false);
            
                // A null package is skipped without copying and is not treated as a failure.
                if (package == null)
                {
                    Log.InfoFormat("Skipped pre-loading of package appKey={0}, version={1}", packageDto.AppKey, packageDto.Version);
                    continue;
                }

                // IsToolbarVersionChanged is true when the package version equals the running
                // toolbar version, so the copy happens only for a different version. It is also
                // skipped when already running from the new directory or when the local toolbar is
                // requested.
                if (IsToolbar(package) && !IsToolbarVersionChanged(packageDto) && !_toolbarDirectoriesProvider.IsRunningFromNewInstallationDirectory && !_commandLineArguments.UseLocalToolbar)
                {
                    // The target directory is cleared first so files from an earlier copy do not
                    // remain beside the new package.
                    _fileSystem.DeleteDirectorySafe(_toolbarDirectoriesProvider.NewExecutionDirectory);
                    _fileSystem.CopyDirectory(package.InstallationDirectory, _toolbarDirectoriesProvider.NewExecutionDirectory);
                    newToolbarVersion = packageDto.Version;
                }

                Log.InfoFormat("Successfully pre-loaded package appKey={0}, version={1}", packageDto.AppKey, packageDto.Version);
            }
            catch (OperationCanceledException) when(cancellationToken.IsCancellationRequested)
            {
                throw;
            }
            catch(Exception ex)
            {
                Log.WarnFormat("Failed to pre-load package appKey={0}, version={1}", ex, packageDto.AppKey, packageDto.Version);
            }
        }

        Log.InfoFormat("Pre-loading completed for manifest version {0}", newManifest.Version);

        // UseNewFolder is true only when a toolbar package was copied, and newToolbarVersion then
        // holds the version of the last one copied.
        return new ToolbarRestartSettings(newToolbarVersion != null, newManifest.Version.ToString(), newToolbarVersion);
    }
    
    private bool IsToolbarVersionChanged(IToolbarUpdatePreloadPackageDto packageDto) => string.Equals(_toolbarVersionProvider.Version, packageDto.Version, StringComparison.InvariantCulture);

    private static bool IsToolbar(IPackage package) => string.Equals(package.AppKey, "TBNG", StringComparison.InvariantCulture);

    private static readonly ILog Log = LogManager.GetLogger<BackgroundUpdateDownloader>();
    private readonly Func<IBackgroundPackageDownloader> _backgroundPackageDownloaderFactory;
    private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
    private readonly IToolbarVersionProvider _toolbarVersionProvider;
    private readonly ICommandLineArguments _commandLineArguments;
    private readonly IFileSystem _fileSystem;
}
