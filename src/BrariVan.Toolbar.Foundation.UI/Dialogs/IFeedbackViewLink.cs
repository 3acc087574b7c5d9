/*
 * Contract for one link in a feedback view: non-null text and image, a command taking the feedback
 * view model, and a Hidden flag.
 */
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IFeedbackViewLink
	{
		[NotNull] string LinkText { get; }
		[NotNull] ImageSource ImageSource { get; }
		ICommand<IFeedbackViewModel> OpenLinkCommand { get; }
		bool Hidden { get; }
	}
}
