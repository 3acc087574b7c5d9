/*
 * Two enums giving a spinner's colour theme and wait-indicator size options.
 */
namespace BrariVan.Toolbar.Foundation.UI.Controls
{
	public enum SpinnerTheme { Light, Dark }
	public enum WaitIndicatorSize { Small, Medium, Large }
}
