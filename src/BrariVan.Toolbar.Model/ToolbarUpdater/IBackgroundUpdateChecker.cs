/*
 * Contract deciding, from the current and new component manifests, whether the update may be
 * applied in the background.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal interface IBackgroundUpdateChecker
{
	bool IsUpdateInBackgroundAllowed( IToolbarComponentManifestDto currentManifest, IToolbarComponentManifestDto newManifest );
}
