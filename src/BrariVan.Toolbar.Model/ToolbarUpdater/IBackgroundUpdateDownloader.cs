/*
 * Contract that downloads the update a manifest describes, with optional cancellation. It returns
 * the settings needed for the following restart.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

internal interface IBackgroundUpdateDownloader
{
	Task< ToolbarRestartSettings > DownloadUpdate(IToolbarComponentManifestDto manifest,CancellationToken cancellationToken = default);
}
