/*
 * Shows a UserMessage as a feedback dialog. Each call creates the view model, lets the caller act
 * on it, and shows it through a dialog service resolved from the factory at that moment. Modal
 * calls await the dialog and map its result to a PopupResult, while ShowAndForget shows it
 * modelessly. ShowAndForget and the overload taking a task-returning action run on the main thread
 * scheduler, while the overload with a startup location runs on the calling thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using BrariVan.Toolbar.Foundation.UI.Threading;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	internal class MessageBoxService : IMessageBoxService
	{
		private static readonly ILog Log = LogManager.GetLogger<MessageBoxService>();

		private readonly IFeedbackViewModelFactory _feedbackViewModelFactory;
		private readonly Func<IDialogService> _dialogServiceFactory;
		private readonly IMainThreadScheduler _mainThreadScheduler;

		public MessageBoxService(
			IFeedbackViewModelFactory feedbackViewModelFactory,
			Func<IDialogService> dialogServiceFactory,
			IMainThreadScheduler mainThreadScheduler)
		{
			_feedbackViewModelFactory = feedbackViewModelFactory;
			_dialogServiceFactory = dialogServiceFactory;
			_mainThreadScheduler = mainThreadScheduler;
		}
		public Task<PopupResult> Show(UserMessage userMessage, Action<IFeedbackViewModel> actionToPerformWhileDialogOpen)
		{
			return Show(userMessage, null, actionToPerformWhileDialogOpen);
		}

		public async Task<PopupResult> Show(UserMessage userMessage, WindowStartupLocation? windowStartupLocation, Action<IFeedbackViewModel> actionToPerformWhileDialogOpen)
		{
			var feedbackViewModel = _feedbackViewModelFactory.Create(userMessage);
			// The action runs synchronously before the dialog is shown.
			actionToPerformWhileDialogOpen?.Invoke(feedbackViewModel);
			var dialogResult = await _dialogServiceFactory().ShowDialog(feedbackViewModel, windowStartupLocation: windowStartupLocation);
			return ToPopupResult(dialogResult);
		}

		public void ShowAndForget(
			UserMessage userMessage,
			Action<IFeedbackViewModel> actionToPerformWhileDialogOpen = null)
		{
			// The task is handed to TaskHelper.IgnoreAwait instead of being awaited, so the caller
			// returns before the dialog appears.
			TaskHelper.IgnoreAwait(_mainThreadScheduler.InvokeAsync(async () =>
			{
				var feedbackViewModel = _feedbackViewModelFactory.Create(userMessage);
				actionToPerformWhileDialogOpen?.Invoke(feedbackViewModel);
				await _dialogServiceFactory().Show(feedbackViewModel);
			}));
		}

		public Task<PopupResult> Show(UserMessage userMessage, Func<IFeedbackViewModel, Task> actionToPerformWhileDialogOpen)
		{
			return _mainThreadScheduler.InvokeAsync(() => ShowAsyncInternal(userMessage, actionToPerformWhileDialogOpen));
		}

		private async Task<PopupResult> ShowAsyncInternal(UserMessage userMessage, Func<IFeedbackViewModel, Task> actionToPerformWhileDialogOpen)
		{
			var feedbackViewModel = _feedbackViewModelFactory.Create(userMessage);
			// The setup task starts before the dialog opens and is only awaited after the dialog
			// closes. If it fails, the error is logged and rethrown, and the dialog result is
			// discarded.
			var setup = actionToPerformWhileDialogOpen(feedbackViewModel);
			var dialogResult = await _dialogServiceFactory().ShowDialog(feedbackViewModel);
			try
			{
				await setup;
			}
			catch (Exception ex)
			{
				Log.Error($"Action failed for dialog {userMessage.MessageTitle}", ex);
				throw;
			}
			return ToPopupResult(dialogResult);
		}

		private static PopupResult ToPopupResult(bool? dialogResult)
		{
			// Only true maps to PrimaryButton; false and null both map to SecondaryButton.
			return dialogResult == true ? PopupResult.PrimaryButton : PopupResult.SecondaryButton;
		}
	}
}
