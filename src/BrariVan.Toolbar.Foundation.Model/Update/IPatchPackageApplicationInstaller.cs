/*
 * Contract for installing a patch package against an origin directory path, reporting
 * IProgressStatus and taking a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public interface IPatchPackageApplicationInstaller
    {
        Task Install(InstallPackageParameters installPackageParameters, string originDirectoryPath, IProgress<IProgressStatus> progress, CancellationToken cancellationToken);
    }
}
