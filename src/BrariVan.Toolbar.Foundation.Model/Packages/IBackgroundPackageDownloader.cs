/*
 * Declares an async, cancellable package fetch by app key; version is optional and null by
 * default.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages;

public interface IBackgroundPackageDownloader
{
    Task<IPackage> GetOrDownloadPackage(string appKey,  string version = null, CancellationToken cancellationToken = default);
}
