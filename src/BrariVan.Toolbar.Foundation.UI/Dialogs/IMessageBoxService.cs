/*
 * Contract for showing a UserMessage and learning which of two buttons was chosen. Overloads let
 * the caller set the startup location or pass a synchronous or asynchronous callback that receives
 * the feedback view model. ShowAndForget returns void, so its result cannot be awaited.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IMessageBoxService
	{
		Task<PopupResult> Show(UserMessage userMessage, Action<IFeedbackViewModel> actionToPerformWhileDialogOpen = null);
		Task<PopupResult> Show(UserMessage userMessage, WindowStartupLocation? windowStartupLocation, Action<IFeedbackViewModel> actionToPerformWhileDialogOpen = null);
		Task<PopupResult> Show(UserMessage userMessage, Func<IFeedbackViewModel, Task> actionToPerformWhileDialogOpen);
		void ShowAndForget(UserMessage userMessage, [CanBeNull] Action<IFeedbackViewModel> actionToPerformWhileDialogOpen = null);
	}
}
