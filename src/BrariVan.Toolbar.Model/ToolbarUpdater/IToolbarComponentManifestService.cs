/*
 * Contract for manifest handling: deriving the current manifest from a target manifest and loading
 * the embedded one. It also decides whether updating to a target may happen in the background.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;

namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
	public interface IToolbarComponentManifestService
	{
		IToolbarComponentManifestDto InitializeCurrentManifest( IToolbarComponentManifestDto targetManifest );
		bool IsUpdateInBackgroundAllowed( IToolbarComponentManifestDto targetManifest );
		IToolbarComponentManifestDto InitializeEmbeddedManifest();
	}
}
