/*
 * Declares installing or updating from OnlinePackageInfo and finding an already installed package
 * by identifier. Both are async, report progress and take a cancellation token.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    public interface IOnlinePackageInstaller
    {
        Task<IPackage> InstallOrUpdate(OnlinePackageInfo onlinePackageInfo, IProgress<IProgressStatus> progressMediator, System.Threading.CancellationToken cancellationToken);
        Task<IPackage> FindInstalled(PackageIdentifier packageIdentifier, IProgress<IProgressStatus> progressMediator, System.Threading.CancellationToken cancellationToken);
    }
}
