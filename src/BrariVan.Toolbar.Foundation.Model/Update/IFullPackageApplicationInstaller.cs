/*
 * Contract for installing a full package that reports IProgressStatus progress and takes a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public interface IFullPackageApplicationInstaller
    {
        Task Install(InstallPackageParameters installPackageParameters, IProgress<IProgressStatus> progress, CancellationToken cancellationToken);
    }
}
