/*
 * Contract with one action that opens the toolbar's logs for viewing.
 */
namespace BrariVan.Toolbar.Model.LogViewer
{
	public interface ILogViewerService
	{
		void OpenLogs();
	}
}
