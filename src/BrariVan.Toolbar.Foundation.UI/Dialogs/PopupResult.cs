/*
 * Two message-box outcomes, naming the primary or secondary button; there is no cancel value.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public enum PopupResult
	{
		PrimaryButton,
		SecondaryButton
	}
}
