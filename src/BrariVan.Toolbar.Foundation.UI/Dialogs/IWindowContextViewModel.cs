/*
 * Contract that gives a view model a settable IWindowContext reference.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IWindowContextViewModel
	{
		IWindowContext WindowContext { get; set; }
	}
}
