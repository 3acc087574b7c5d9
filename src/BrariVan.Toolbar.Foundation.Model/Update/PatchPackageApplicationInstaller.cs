/*
 * Installs a patch into a fresh directory through IInstaller.InstallPatchAsync and cleans up on
 * failure. Install first deletes any existing target directory, then forwards progress after
 * converting it to IProgressStatus. If the install throws or is cancelled, it deletes the partly
 * written directory again before rethrowing.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Update;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;


namespace BrariVan.Toolbar.Foundation.Model.Update
{
    internal class PatchPackageApplicationInstaller : IPatchPackageApplicationInstaller
    {
        private static readonly ILog Log = LogManager.GetLogger<PatchPackageApplicationInstaller>();

        private readonly IInstaller _installer;

        public PatchPackageApplicationInstaller(IInstaller installer)
        {
            if (installer == null) { throw new ArgumentNullException("installer"); }
            _installer = installer;
        }

        public async Task Install(
            InstallPackageParameters installPackageParameters,
            string originDirectoryPath,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken)
        {
            // Clearing the target first means the patch always starts from an empty directory;
            // anything already there, including a previous install, is lost.
            DeleteDirIfExists(installPackageParameters.InstallDirectoryPath);

            try
            {
                var installerProgress = new Progress<IInstallationProgress>(installationProgress => progress.Report(InstallationProgressConverter.Convert(installationProgress)));


                IInstallationReport statistics = await _installer.InstallPatchAsync(installPackageParameters, originDirectoryPath, installerProgress, cancellationToken);

                Log.InfoFormat("Installation completed successfully. Statistics: {0}", statistics);
            }
            catch
            {
                // The bare catch also covers cancellation, so a cancelled patch leaves no target
                // directory behind; the original exception is rethrown unchanged.
                DeleteDirIfExists(installPackageParameters.InstallDirectoryPath);
                throw;
            }
        }

        private static void DeleteDirIfExists(string path)
        {
            if (Directory.Exists(path))
            {
                Log.DebugFormat("Deleting directory {0}", path);
                // The recursive delete removes every file and subdirectory under the path.
                Directory.Delete(path, true);
            }
        }
    }
}
