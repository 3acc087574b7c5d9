/*
 * Public enum of two dialog themes, Light and Night, used by IDialogViewModel.
 */
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	[PublicAPI]
	public enum Theme { Light, Night }
}
