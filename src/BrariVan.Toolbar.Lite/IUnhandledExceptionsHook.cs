/*
 * Contract for showing an error message box, with shutdown requested by default.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite
{
	public interface IUnhandledExceptionsHook
	{
		IMessageBoxService MessageBoxService { get; set; }
		void ShowErrorMessageBox(bool requiersShutdown = true);
	}
}
