/*
 * Both install calls take the package parameters, report IInstallationProgress, accept a
 * cancellation token and answer with an IInstallationReport; the patch call also needs the origin
 * directory path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Update
{

    /// <summary>
    /// Installs packages, either full ones of of patch type
    /// </summary>
    public interface IInstaller
    {
        Task<IInstallationReport> InstallPackageAsync(InstallPackageParameters installPackageParameters, IProgress<IInstallationProgress> installationProgress, CancellationToken cancellationToken);

        Task<IInstallationReport> InstallPatchAsync(InstallPackageParameters installPackageParameters, string originDirectoryPath, IProgress<IInstallationProgress> installProgress, CancellationToken cancellationToken);
    }
}
