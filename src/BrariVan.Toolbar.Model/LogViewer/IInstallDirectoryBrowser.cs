/*
 * Contract with one action that opens the install directory in the system file explorer.
 */
namespace BrariVan.Toolbar.Model.LogViewer
{
	public interface IInstallDirectoryBrowser
	{
		void OpenInExplorer();
	}
}
