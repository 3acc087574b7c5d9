/*
 * Loads the toolbar component manifest for a given version; cancellation defaults to none.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public interface IToolbarComponentManifestServiceClient
    {
        Task<IToolbarComponentManifestDto> LoadManifest(string version, CancellationToken cancellationToken = default(CancellationToken));
    }
}
