/*
 * Contract that creates a non-null feedback view model from a UserMessage. GetCurrent carries no
 * non-null annotation.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IFeedbackViewModelFactory
	{
		[NotNull] IFeedbackViewModel Create(UserMessage userMessage);
		IFeedbackViewModel GetCurrent();
	}
}
