/*
 * Local store for toolbar component manifests. It keeps a current copy and an updated copy, each
 * of which can be saved and loaded, plus an embedded manifest that can only be loaded.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;

namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public interface ILocalToolbarComponentManifestCache
    {
        IToolbarComponentManifestDto LoadCurrentManifest();
        IToolbarComponentManifestDto LoadUpdatedOrCurrentManifest();
        IToolbarComponentManifestDto LoadEmbeddedManifest();
        void SaveCurrentManifest(IToolbarComponentManifestDto manifest);
        void SaveUpdatedManifest(IToolbarComponentManifestDto manifest);
    }
}
