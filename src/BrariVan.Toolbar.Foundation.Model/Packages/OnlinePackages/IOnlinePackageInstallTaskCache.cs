using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    /// <summary>
    /// The running package installs, shared by key.
    /// </summary>
    internal interface IOnlinePackageInstallTaskCache : ITaskCache<IPackage, IProgressStatus>
    {
    }
}
