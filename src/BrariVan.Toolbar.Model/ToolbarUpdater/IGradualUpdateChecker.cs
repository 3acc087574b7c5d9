/*
 * Contract that asynchronously decides whether a restart is needed, from the current manifest, the
 * session and the last login name.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
	public interface IGradualUpdateChecker
	{
		Task< bool > IsRestartRequired( IToolbarComponentManifestDto currentManifest, ISession session, string lastLoginName );
	}
}
