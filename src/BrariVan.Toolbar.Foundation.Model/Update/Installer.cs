/*
 * Downloads an update package and installs it, either as a full install or as a patch applied to
 * an existing directory. Both public methods feed one private workflow. For patches it checks the
 * origin directory, then checks disk space and downloads the zip to a unique temporary folder. It
 * keeps a copy as the repair backup when the target is the toolbar's own directory, runs the
 * package or patch installer, and deletes the zip. An InstallationReport collects timings,
 * statistics and errors. Failures other than disk-full or cancellation are wrapped in an
 * InstallationException that carries the report. Progress is reported first as Downloading
 * percentages, then as Installing percentages.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.Installation;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
    [ManualRegistration]
    internal class Installer : IInstaller
    {
        private readonly IFileDownloadService _fileDownloadService;
        private readonly IPackageInstaller _packageInstaller;
        private readonly IPatchInstaller _patchInstaller;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Invoked on each install to get the handler that runs the disk space check.
        /// </summary>
        private readonly Func<IAppInstallationErrorHandlerFactory> _appInstallationErrorHandlerFactory;
        private static readonly ILog Log = LogManager.GetLogger<Installer>();
        /// <summary>
        /// Used as the HResult of the IOException thrown when the pre-download space check fails.
        /// </summary>
        private const int InSufficientDiskSpaceErrorCode = unchecked((int)0x80070070); // from Windows com

        public Installer(IFileDownloadService fileDownloadService, IPackageInstaller packageInstaller, IPatchInstaller patchInstaller, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileSystem fileSystem, Func<IAppInstallationErrorHandlerFactory> appInstallationErrorHandlerFactory)
        {
            Argument.RequireNotNull(fileDownloadService, "fileDownloadService");
            Argument.RequireNotNull(packageInstaller, "packageInstaller");
            Argument.RequireNotNull(patchInstaller, "patchInstaller");
            Argument.RequireNotNull(toolbarDirectoriesProvider, "toolbarDirectoriesProvider");
            Argument.RequireNotNull(fileSystem, "fileSystem");

            _fileDownloadService = fileDownloadService;
            _packageInstaller = packageInstaller;
            _patchInstaller = patchInstaller;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
            _appInstallationErrorHandlerFactory = appInstallationErrorHandlerFactory;
        }

        public Task<IInstallationReport> InstallPackageAsync(InstallPackageParameters installPackageParameters, IProgress<IInstallationProgress> installProgress, CancellationToken cancellationToken)
        {
            // Full installs never read the origin directory, so this fixed path is only logged and
            // passed along.
            return InstallPackageAsync(installPackageParameters, "c:\\", InstallationType.FullInstallation, installProgress, cancellationToken);

        }

        public Task<IInstallationReport> InstallPatchAsync(InstallPackageParameters installPackageParameters, string originDirectoryPath, IProgress<IInstallationProgress> installProgress, CancellationToken cancellationToken)
        {
            return InstallPackageAsync(installPackageParameters, originDirectoryPath, InstallationType.PatchInstallation, installProgress, cancellationToken);
        }

        private async Task<IInstallationReport> InstallPackageAsync(InstallPackageParameters installPackageParameters, string originDirectoryPath, InstallationType installationType, IProgress<IInstallationProgress> installProgress, CancellationToken cancellationToken)
        {
            Argument.RequireNotNull(installPackageParameters, nameof(installPackageParameters));

            Log.Info("Installing package workflow started.");
            Log.InfoFormat(".. package uri: {0}", installPackageParameters.OnlinePackageInfo.Source.Uri);
            Log.InfoFormat(".. package version: {0}", installPackageParameters.OnlinePackageInfo.PackageIdentifier.Version);
            Log.DebugFormat(".. install directory path: {0}", installPackageParameters.InstallDirectoryPath);
            Log.DebugFormat(".. package size: {0}", installPackageParameters.OnlinePackageInfo.Source.Length);
            Log.DebugFormat(".. package hash: {0}", installPackageParameters.OnlinePackageInfo.Source.Hash);
            Log.DebugFormat(".. origin directory path: {0}", originDirectoryPath);
            Log.DebugFormat(".. installation type: {0}", installationType);

            var uri = installPackageParameters.OnlinePackageInfo.Source.Uri;

            //Check Origin Directory Path
            if (installationType == InstallationType.PatchInstallation && !Directory.Exists(originDirectoryPath))
            {
                // Only patch installs need an existing origin, since the patch installer reads
                // from it; this throws before any download starts or any report exists.
                Log.ErrorFormat("originDirectoryPath does not exist: " + originDirectoryPath);
                throw new ArgumentException("originDirectoryPath does not exist: " + originDirectoryPath);
            }

            // Each install gets its own temporary directory, created here if the provider returned
            // a path that does not exist yet.
            var downloadDirectory = _toolbarDirectoriesProvider.GetUniqueTempDirectoryPath();
            if (!Directory.Exists(downloadDirectory))
            {
                Log.DebugFormat("Download directory does not exist - creating. ({0})", downloadDirectory);
                Directory.CreateDirectory(downloadDirectory);
            }

            
            var packageInstallationReport = new InstallationReport(uri, installationType);

            // The duration is stopped only at the end of this method, after a successful install.
            packageInstallationReport.StartMeasureFullInstallDuration();

            // A random GUID in "N" form (32 hex digits without hyphens) gives each download its
            // own file name.
            string downloadPackageName = Guid.NewGuid().ToString("N") + ".zip";
            string downloadPackagePath = Path.Combine(downloadDirectory, downloadPackageName);
            try
            {
                Log.InfoFormat("Downloading package from {0}.", uri);
                // Progress<int> captures the synchronization context current at construction, if
                // any, and posts each report there, even though later awaits use
                // ConfigureAwait(false).
                var progress = new Progress<int>(percent => {
                        installProgress.Report(new InstallationProgress(InstallationState.Downloading, percent));
                    }
                );

                var checksum = installPackageParameters.OnlinePackageInfo.Source.Hash;
                var length = installPackageParameters.OnlinePackageInfo.Source.Length;
                var downloadFileInfo = new FileDownloadInfo(uri, downloadPackagePath, length, checksum);
                // The space check runs before the download. A positive result throws an
                // IOException inside this try, so it passes through the catch below like any other
                // download failure.
                if (_appInstallationErrorHandlerFactory.Invoke().InsufficientDiskSpaceError(uri.ToString(), downloadPackagePath, length))
                {
                    throw new IOException("insufficient disk space", InSufficientDiskSpaceErrorCode);
                }

                // The expected length and checksum reach the download service inside
                // downloadFileInfo.
                var downloadResult = await _fileDownloadService
                    .DownloadAsync(downloadFileInfo, cancellationToken, progress, false, false)
                    .ConfigureAwait(false);
                var downloadStats = downloadResult.Statistics;
                packageInstallationReport.DownloadStatistics = downloadStats;
                Log.InfoFormat("Downloaded package from {0} to {1}. Report: {{{2}}}", uri, downloadPackagePath, string.Join(", ", downloadStats));
            }
            catch (Exception ex)
            {
                // Disk-full and cancelled cases are rethrown unchanged, with no error set on the
                // report; anything else becomes an InstallationException with status
                // DownloadPackageFailed.
                if (ex.IsDiskFull())
                {
                    Log.InfoFormat("Installing package failed due insufficient disk space: {0}", uri);
                    throw;
                }
                // A TaskCanceledException counts as cancellation only when this token was
                // cancelled; otherwise it is wrapped as a download failure.
                if (cancellationToken.IsCancellationRequested && ex is TaskCanceledException)
                {
                    Log.InfoFormat("Installing package canceled {0}", uri);
                    throw;
                }
                else
                {
                    Log.ErrorFormat("Error downloading package: {0}", ex.Message);
                    string errorMessage = string.Format("An error occurred while downloading the package '{0}'", uri);
                    packageInstallationReport.SetError(errorMessage, ex, InstallationStatus.DownloadPackageFailed);

                    throw new InstallationException(errorMessage, ex, packageInstallationReport);
                }
            }

            try
            {
                // The repair backup is taken only when installing into the current or the new
                // execution directory. A failure here is logged and swallowed, so the install
                // still goes ahead.
                if (IsToolbarPackageInstall(installPackageParameters))
                {
                    SaveRepairPackageIfNotExist(downloadPackagePath);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while saving the downloaded auto-update package as backup for repairs", ex);
            }
            

            
            string installDirectory = installPackageParameters.InstallDirectoryPath;
            // Follows the same pattern as the download progress, now tagged Installing, with
            // percent values supplied by the installer.
            var installationProgress = new Progress<int>(percent => {
                    installProgress.Report(new InstallationProgress(InstallationState.Installing, percent));
                }
            );

            try
            {
                Log.InfoFormat("Installing package to {0}.", installDirectory);
                IPackageInstallationStatistics packageInstallerStats;
                // Full installs unpack into installDirectory; patch installs also read
                // originDirectoryPath, the directory the patch is applied to.
                if (installationType == InstallationType.FullInstallation)
                {
                    packageInstallerStats = await _packageInstaller.InstallAsync(installDirectory, downloadPackagePath, installationProgress).ConfigureAwait(false);
                }
                else 
                {
                    packageInstallerStats = await _patchInstaller.InstallAsync(originDirectoryPath, installDirectory, downloadPackagePath, installationProgress).ConfigureAwait(false);
                }
                packageInstallationReport.PackageInstallationStatistics = packageInstallerStats;
                Log.InfoFormat("Successfully installed package to {0}. Report: {{{1}}}", installDirectory, string.Join(", ", packageInstallerStats));
            }
            catch (Exception ex)
            {
                Log.Error("Error installing package", ex);
                // Unlike in the download step, cancellation is not singled out here; it is wrapped
                // with status LocalInstallationFailed like any other error that is not disk-full.
                if (ex.IsDiskFull())
                {
                    Log.InfoFormat("Installing package failed due insufficient disk space: {0}", uri);
                    throw;
                }
                string errorMessage = string.Format("An error occurred while installing the package '{0}'", uri);
                packageInstallationReport.SetError(errorMessage, ex, InstallationStatus.LocalInstallationFailed);
                throw new InstallationException(errorMessage, ex, packageInstallationReport);
            }
            finally
            {
                // The finally block runs after success, after wrapped errors and after rethrows
                // alike, so the downloaded zip is removed however the install step ends.
                if (File.Exists(downloadPackagePath))
                {
                    Log.DebugFormat("Delete package from download folder: {0}", downloadPackagePath);
                    File.Delete(downloadPackagePath);
                }
            }

            // This is reached only when both the download and the install succeeded; the report is
            // marked successful before its total duration is stopped.
            packageInstallationReport.InstallationSuccess();

            packageInstallationReport.StopMeasureFullInstallDuration();

            return packageInstallationReport;
        }

        private void SaveRepairPackageIfNotExist(string packagePath)
        {
            // An existing backup is never replaced, so the first toolbar package saved here stays
            // the repair copy; the overwrite flag only matters if the file appears between the
            // check and the copy.
            if (!_fileSystem.FileExists(_toolbarDirectoriesProvider.InstallBackupPackage))
            {
                Log.InfoFormat("Install backup package doesn't exist. Saving the download package as backup for repairs to '{0}'", _toolbarDirectoriesProvider.InstallBackupPackage);
                _fileSystem.CopyFile(packagePath, _toolbarDirectoriesProvider.InstallBackupPackage, true);
            }
        }

        private bool IsToolbarPackageInstall(InstallPackageParameters installPackageParameters)
        {
            // This is plain string equality, case-sensitive and without normalising, so a path
            // that differs only in letter case or by a trailing separator does not count as the
            // toolbar's directory.
            return installPackageParameters.InstallDirectoryPath == _toolbarDirectoriesProvider.ExecutionDirectory
                || installPackageParameters.InstallDirectoryPath == _toolbarDirectoriesProvider.NewExecutionDirectory;
        }
    }
}
