/*
 * Task cache for install tasks that yield an IPackage and report IProgressStatus; it adds no
 * members.
 */
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    [ManualRegistration]
    internal sealed class OnlinePackageInstallTaskCache : 
        TaskCache<IPackage, IProgressStatus>, IOnlinePackageInstallTaskCache 
    {
    }
}
